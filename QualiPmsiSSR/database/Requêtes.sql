--l1: Séjours dont le GME n'a pas de GMT
select distinct Sejour.FINESS, Sejour.Numero, Sejour.GME, Sejour.DateDebut, Sejour.DateFin from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.{1} T on Sejour.GME=T.GME where T.Code is null and {2} order by Sejour.FINESS, Sejour.Numero

--l1: RHS dont le code retour n'est pas nul
select RHS.FINESS, RHS.NumSejour, RHS.Annee, RHS.Semaine, RHS.GME, RHS.CodeRetour, C.Libelle from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join CodeRetour C on RHS.CodeRetour=C.Code where RHS.CodeRetour <> 0 and {2} order by RHS.FINESS, RHS.NumSejour, RHS.Annee, RHS.Semaine

--l1: RHS sans acte CSARR
select RHS.FINESS, RHS.NumSejour, RHS.Annee, RHS.Semaine, RHS.NbJourPresent from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where RHS.ID not in (select RHS_ID from ActeCSARR) and {2} order by RHS.FINESS, RHS.NumSejour, RHS.Annee, RHS.Semaine

--l2: Nombre de séjours par GME
select Sejour.GME, count(distinct Sejour.FINESS || '-' || Sejour.Numero) as Séjours from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where {2} group by Sejour.GME order by Séjours desc

--l2: Journées de présence par unité médicale
select RHS.UM, count(*) as RHS, sum(RHS.NbJourPresent) as Journées from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where {2} group by RHS.UM order by RHS.UM
